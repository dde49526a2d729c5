# BRASATEC::ZaldeVia::Perltools, the program's Perl toolbox: the package that perltools8.pl.cs
# (class Perltools) wraps. The PerlRuntime interpreter loads it from beside the program.
package BRASATEC::ZaldeVia::Perltools;

use strict;
use warnings;

# The caller's System.Random while GetDataGeneratorLogicValue runs. The logic that AcbcSettings.TestDesign.cs
# writes spells the package BRASATEC::ZALDEVIA::Perltools, so that name is the same variable.
our $SystemRandom;
{ no warnings 'once'; *BRASATEC::ZALDEVIA::Perltools::SystemRandom = *SystemRandom; }

# The other values of the current GetDataGeneratorLogicValue call, for the logic to read.
our ($Xml, $FieldName, $RespNumber, $PageNumber, $Answers);

my $StudyFileId = '__BRASATEC_Web_Study_File__';

# Text of an HTML fragment: comments, scripts, styles and tags go, runs of white space become one
# space, line breaks and block ends become CRLF, entities are decoded, and the ends are trimmed.
sub StripHtml {
    my ($self, $text) = @_;
    return '' unless defined $text;
    $text =~ s/<!--.*?-->//gs;
    $text =~ s/<(script|style)\b.*?<\/\1\s*>//gis;
    $text =~ s/\s+/ /g;
    $text =~ s/\s*<(br|\/p|\/div|\/li|\/tr|\/h[1-6]|\/table)\b[^>]*>\s*/\r\n/gi;
    $text =~ s/<[^>]*>//g;
    my %entities = (nbsp => ' ', amp => '&', lt => '<', gt => '>', quot => '"', apos => "'");
    $text =~ s/&(nbsp|amp|lt|gt|quot|apos);/$entities{lc $1}/gi;
    $text =~ s/&#x([0-9a-f]+);/chr(hex $1)/gie;
    $text =~ s/&#(\d+);/chr($1)/ge;
    $text =~ s/^[ \t]+|[ \t]+$//gm;
    $text =~ s/^\s+|\s+$//g;
    return $text;
}

# The value of a data-generator field from its logic: an expression of RANGE, INTEGER, DECIMAL,
# MASK, REGEX and VALUE (as CDataGeneratorFieldLogic writes it), or the Perl of a "begin
# unverified perl ... end unverified" block, run as the body of a sub. Random draws come from the
# caller's Random, so the values follow its sequence.
sub GetDataGeneratorLogicValue {
    my ($self, $xml, $random, $fieldname, $respnumber, $pagenumber, $answers, $logic) = @_;
    local ($SystemRandom, $Xml, $FieldName, $RespNumber, $PageNumber, $Answers)
        = ($random, $xml, $fieldname, $respnumber, $pagenumber, $answers);
    $logic =~ s/^\s*begin\s+unverified\s+perl\b//i;
    $logic =~ s/\bend\s+unverified\s*$//i;
    my $sub = eval "package BRASATEC::ZaldeVia::Perltools::Logic; no strict; sub {\n$logic\n}";
    die "Error in the logic of $fieldname: $@" unless $sub;
    my $value = $sub->();
    return defined $value ? "$value" : undef;
}

# The study page the survey shows for page $intPageNum.
sub Preview {
    my ($self, $strStudyName, $strQSTPath, $intPreview, $intPageNum) = @_;
    return StudyPage($strStudyName, $strQSTPath, "Page $intPageNum" . ($intPreview ? ' (preview)' : ''));
}

sub StudyToHTML {
    my ($self, $strStudyName, $strQstPath, $blnShowQuestionNames, $blnShowVariableNames, $blnForHTML, $strGraphicsFolderName) = @_;
    my $page = StudyPage($strStudyName, $strQstPath, 'Questionnaire');
    $page =~ s/<head>/<head><base href="$strGraphicsFolderName\/">/ if $blnForHTML && $strGraphicsFolderName;
    return $page;
}

# The version a study of an older format was written with, or '' when the file is not one this
# package can convert. Only the current format (first line the study file id) is known, and it
# needs no conversion.
sub CanConvert {
    my ($self, $strQSTPath) = @_;
    return '';
}

sub Convert {
    my ($self, $strQSTPath) = @_;
    return "No converter is known for the format of $strQSTPath.";
}

# A simple page with the study's name, its file versions and $what.
sub StudyPage {
    my ($name, $path, $what) = @_;
    my @lines;
    if (open(my $fh, '<:encoding(UTF-8)', $path)) {
        for (1 .. 3) { my $l = <$fh>; last unless defined $l; $l =~ s/\s+$//; push @lines, $l; }
        close $fh;
    }
    my $about = @lines == 3 && $lines[0] eq $StudyFileId
        ? "Study file format $lines[1], written by version $lines[2]."
        : "The study file could not be read.";
    return '<html><head><title>' . Html($name) . '</title></head><body><h1>' . Html($name)
        . '</h1><h2>' . Html($what) . '</h2><p>' . Html($about) . "</p></body></html>";
}

sub Html {
    my ($s) = @_;
    $s = '' unless defined $s;
    $s =~ s/&/&amp;/g; $s =~ s/</&lt;/g; $s =~ s/>/&gt;/g; $s =~ s/"/&quot;/g;
    return $s;
}

# The functions the data-generator logic calls.
package BRASATEC::ZaldeVia::Perltools::Logic;

use strict;
use warnings;

# A whole number from 0 to $n - 1, drawn from the caller's Random.
sub Draw { my ($n) = @_; return $BRASATEC::ZaldeVia::Perltools::SystemRandom->Next(int $n); }

sub Places { my ($n) = @_; return $n =~ /\.(\d+)$/ ? length $1 : 0; }

# A value from $from to $to: whole numbers, decimals to the places the bounds show, or letters.
sub RANGE {
    my ($from, $to) = @_;
    ($from, $to) = ($to, $from) if $from =~ /^-?[\d.]+$/ && $to =~ /^-?[\d.]+$/ && $from > $to;
    return chr(ord($from) + Draw(ord($to) - ord($from) + 1)) if $from !~ /^-?[\d.]+$/;
    my $places = Places($from) > Places($to) ? Places($from) : Places($to);
    my $scale = 10 ** $places;
    my $low = int($from * $scale + ($from < 0 ? -0.5 : 0.5));
    my $high = int($to * $scale + ($to < 0 ? -0.5 : 0.5));
    return sprintf("%.${places}f", ($low + Draw($high - $low + 1)) / $scale);
}

sub INTEGER { my ($min, $max) = @_; return RANGE(int $min, int $max); }

sub DECIMAL {
    my ($min, $max, $places) = @_;
    return RANGE(sprintf("%.${places}f", $min), sprintf("%.${places}f", $max)) if $places > 0;
    return RANGE(int $min, int $max);
}

# The answer already given to $name, in the current loop when the field is in one.
sub VALUE {
    my ($name) = @_;
    my $answers = $BRASATEC::ZaldeVia::Perltools::Answers;
    return undef unless $answers;
    return $answers->get_Item($name) if $answers->ContainsKey($name);
    my ($suffix) = $BRASATEC::ZaldeVia::Perltools::FieldName =~ /(\.[\d.]+)$/;
    return $answers->get_Item($name . $suffix) if defined $suffix && $answers->ContainsKey($name . $suffix);
    return undef;
}

my @Digits = ('0' .. '9');
my @Letters = ('a' .. 'z', 'A' .. 'Z');
my @Word = (@Letters, @Digits, '_');
my @Space = (' ');
my @Printable = map { chr } 32 .. 126;

sub Pick { my @set = @_; return $set[Draw(scalar @set)]; }

# Text for a mask in the manner of .NET's MaskedTextBox: 0, 9 and # a digit, L and ? a letter,
# A and a a letter or digit, & and C any character, > upper case, < lower case, | neither, \ the
# next character as it is; other characters stand for themselves.
sub MASK {
    my ($mask) = @_;
    my ($out, $case) = ('', '');
    my @c = split //, $mask;
    for (my $i = 0; $i < @c; $i++) {
        my $c = $c[$i];
        my $ch;
        if ($c eq '\\' && $i + 1 < @c) { $out .= $c[++$i]; next; }
        if ($c eq '>' || $c eq '<') { $case = $c; next; }
        if ($c eq '|') { $case = ''; next; }
        if ($c =~ /[09#]/) { $ch = Pick(@Digits); }
        elsif ($c =~ /[L?]/) { $ch = Pick(@Letters); }
        elsif ($c =~ /[Aa]/) { $ch = Pick(@Letters, @Digits); }
        elsif ($c =~ /[&C]/) { $ch = Pick(@Printable); }
        else { $out .= $c; next; }
        $ch = $case eq '>' ? uc $ch : $case eq '<' ? lc $ch : $ch;
        $out .= $ch;
    }
    return $out;
}

# Text that the regular expression matches: literals, ., classes ([...], \d, \w, \s and their
# negations), groups with alternatives, and the quantifiers ?, *, +, {n}, {n,} and {n,m}
# (open-ended ones repeat at most four more times). Anchors are left out.
sub REGEX {
    my ($re) = @_;
    my $pos = 0;
    my $out = RegexAlternatives(\$re, \$pos);
    die "Unmatched ) in REGEX('$re')\n" if $pos < length $re;
    return $out;
}

sub RegexAlternatives {
    my ($re, $pos) = @_;
    my @branches = ([]);
    while ($$pos < length $$re) {
        my $c = substr($$re, $$pos, 1);
        last if $c eq ')';
        if ($c eq '|') { $$pos++; push @branches, []; next; }
        my $atom = RegexAtom($re, $pos);
        my ($min, $max) = RegexQuantifier($re, $pos);
        push @{$branches[-1]}, [$atom, $min, $max];
    }
    my $branch = $branches[@branches > 1 ? Draw(scalar @branches) : 0];
    my $out = '';
    foreach my $part (@$branch) {
        my ($atom, $min, $max) = @$part;
        my $count = $min + ($max > $min ? Draw($max - $min + 1) : 0);
        $out .= $atom->() for 1 .. $count;
    }
    return $out;
}

# A sub that makes one match of the atom at $$pos.
sub RegexAtom {
    my ($re, $pos) = @_;
    my $c = substr($$re, $$pos++, 1);
    if ($c eq '(') {
        $$pos += 2 if substr($$re, $$pos, 2) eq '?:';
        my $start = $$pos;
        my $depth = 1;
        while ($$pos < length $$re) {
            my $g = substr($$re, $$pos++, 1);
            if ($g eq '\\') { $$pos++; }
            elsif ($g eq '[') { RegexClass($re, $pos); }
            elsif ($g eq '(') { $depth++; }
            elsif ($g eq ')' && --$depth == 0) { last; }
        }
        die "Unmatched ( in REGEX('$$re')\n" if $depth;
        my $group = substr($$re, $start, $$pos - 1 - $start);
        return sub { my $p = 0; return RegexAlternatives(\$group, \$p); };
    }
    if ($c eq '[') {
        my @set = RegexClass($re, $pos);
        return sub { return Pick(@set); };
    }
    return sub { return Pick(@Printable); } if $c eq '.';
    return sub { return ''; } if $c eq '^' || $c eq '$';
    if ($c eq '\\') {
        my @set = RegexEscape(substr($$re, $$pos++, 1));
        return sub { return Pick(@set); };
    }
    return sub { return $c; };
}

sub RegexEscape {
    my ($c) = @_;
    my %sets = (d => \@Digits, w => \@Word, s => \@Space);
    return @{$sets{$c}} if $sets{$c};
    if ($sets{lc $c}) { my %in = map { $_ => 1 } @{$sets{lc $c}}; return grep { !$in{$_} } @Printable; }
    return ("\t") if $c eq 't';
    return ("\n") if $c eq 'n';
    return ($c);
}

sub RegexClass {
    my ($re, $pos) = @_;
    my $negate = substr($$re, $$pos, 1) eq '^' ? $$pos++ : 0;
    my @set;
    my $first = 1;
    while ($$pos < length $$re) {
        my $c = substr($$re, $$pos++, 1);
        last if $c eq ']' && !$first;
        $first = 0;
        my @from = $c eq '\\' ? RegexEscape(substr($$re, $$pos++, 1)) : ($c);
        if (@from == 1 && substr($$re, $$pos, 1) eq '-' && substr($$re, $$pos + 1, 1) ne ']') {
            my $to = substr($$re, $$pos + 1, 1);
            $$pos += 2;
            push @set, map { chr } ord($from[0]) .. ord($to);
        } else {
            push @set, @from;
        }
    }
    return @set unless $negate;
    my %in = map { $_ => 1 } @set;
    return grep { !$in{$_} } @Printable;
}

sub RegexQuantifier {
    my ($re, $pos) = @_;
    my $c = substr($$re, $$pos, 1);
    my $start = $$pos;
    my ($min, $max) = (1, 1);
    if ($c eq '?') { ($min, $max) = (0, 1); $$pos++; }
    elsif ($c eq '*') { ($min, $max) = (0, 4); $$pos++; }
    elsif ($c eq '+') { ($min, $max) = (1, 5); $$pos++; }
    elsif (substr($$re, $$pos) =~ /^\{(\d+)(,(\d*))?\}/) {
        ($min, $max) = ($1, defined $2 ? (length $3 ? $3 : $1 + 4) : $1);
        $$pos += length $&;
    }
    $$pos++ if $$pos > $start && substr($$re, $$pos, 1) eq '?';
    return ($min, $max);
}

1;
