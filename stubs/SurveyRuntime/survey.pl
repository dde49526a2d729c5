#!/usr/bin/perl
# Stands in for the survey runtime that a published survey runs on its web server (the survey's CGI
# script). It reads the questionnaire the program writes (admin/STUDY_qst.cgi beside it, CQstWriter's
# format, with the list names in admin/STUDY_lists.txt), serves each page's questions as an HTML
# form whose fields carry the names the program's data generator answers (CDataGeneratorResponder),
# describes the page's data fields for it in a <script id="zv_fields"> block, and stores the answers in admin/STUDY.sqlite, table STUDY_data1 (one
# row a respondent), where CTestManager.GetTestData reads them. Needs DBI and DBD::SQLite.
# Form fields: zv_resp (respondent number) and zv_page (the page answered) are hidden; no zv_resp
# starts a new respondent. zv_test carries the test-mode settings (CRunSurveyOptions.ToPerlTestModeSettings):
# of those, the skip-to question, show question names and remove terminate are used; the stand-in has
# no skip logic or randomization to remove. Handles start, select, numeric, open-end, text and
# terminate questions.
use strict;
use warnings;
use DBI;
use File::Basename qw(dirname);

# Keys of the questionnaire writer's key table (InitHash) that this script reads; the header's
# seventh field is 0 when the file was written with the plain key names.
my %CODE = (name => '_bgt', type => '_bgu', offset => '_w', questions => '_g', required => '_bdq',
    min => '_bgp', max => '_aop', na => '_aod', decimal => '_aoe', header1 => '_bfd', header2 => '_bfi',
    body => '_aym', footer => '_bfs', text => '_bft', list_name => '_bcs', items => '_fy', value => '_bcm',
    parent => '_gt');
my %TYPE = (1 => 'start', 2 => 'select', 3 => 'numeric', 4 => 'openend', 5 => 'text', 6 => 'terminate');

my $admin = dirname($ENV{SCRIPT_FILENAME} || $0) . '/admin';
my ($qst) = glob("$admin/*_qst.cgi");
die "No questionnaire (*_qst.cgi) in $admin\n" unless $qst;

my %K;
my ($study, $pages) = read_questionnaire($qst);
my %in = read_form();
my $dbh = open_data("$admin/$study.sqlite", "${study}_data1", $pages);

my @test = split /,/, $in{zv_test} // '', -1;
my ($resp, $page) = ($in{zv_resp}, $in{zv_page} || 0);
if (!$resp) {
    $dbh->do("INSERT INTO `${study}_data1` (sys_StartTime, sys_RespStatus) VALUES (?, 2)", undef, time);
    $resp = $dbh->last_insert_id(undef, undef, "${study}_data1", 'sys_RespNum');
    ($page) = grep { grep { $_->{name} eq $test[0] } @{ $pages->[$_] } } 0 .. $#$pages if length($test[0] // '');
    $page //= 0;
}
else {
    store_answers($pages->[$page - 1], $resp) if $page >= 1 && $page <= @$pages;
}
$page++;
my $last = $page > @$pages || (!$test[8] && grep { $_->{kind} eq 'terminate' } @{ $pages->[$page - 1] || [] });
if ($last) {
    $dbh->do("UPDATE `${study}_data1` SET sys_EndTime=?, sys_RespStatus=5 WHERE sys_RespNum=?", undef, time, $resp);
}
$dbh->disconnect;
print_page($page > @$pages ? [] : $pages->[$page - 1], $resp, $page, $last);
exit 0;

# Returns the study name and the pages, each a list of questions {name, kind, detail, vars}.
sub read_questionnaire {
    my ($file) = @_;
    open my $fh, '<:raw', $file or die "$file: $!\n";
    my $all = do { local $/; <$fh> };
    close $fh;
    my ($header, $offsets) = split /\n/, $all, 3;
    my @head = split /,/, $header;
    %K = $head[6] ? %CODE : map { $_ => $_ } keys %CODE;
    my @off = map { $_ + 0 } split /,/, $offsets;
    my $lists = $off[0] ? section($all, $off[0]) : {};
    $lists = list_names($lists, dirname($file) . "/$head[0]_lists.txt") if ref $lists eq 'ARRAY';
    my @pages;
    for my $pg (@{ section($all, length($header) + length($offsets) + 2) }) {
        my @quests;
        for my $q (@{ $pg->{ $K{questions} } }) {
            my $kind = $TYPE{ $q->{ $K{type} } } || 'other';
            my $detail = $q->{ $K{offset} } ? section($all, $q->{ $K{offset} }) : {};
            push @quests, question($q->{ $K{name} }, $kind, $detail, $lists);
        }
        push @pages, \@quests;
    }
    return ($head[0], \@pages);
}

# One section: the Perl data the writer put at byte offset $pos, up to its delimiter line.
sub section {
    my ($all, $pos) = @_;
    my $end = index($all, "\n<\0", $pos);
    my $text = substr($all, $pos, $end - $pos);
    no strict;
    my $value = eval $text;
    die "Questionnaire section at $pos: $@\n" if $@;
    return $value;
}

# A question with its data variables: [column, kind of answer].
sub question {
    my ($name, $kind, $d, $lists) = @_;
    my $q = { name => $name, kind => $kind, detail => $d, vars => [] };
    if ($kind eq 'select') {
        $q->{subtype} = $d->{ $K{type} };
        $q->{options} = list_items($lists, $d->{ $K{list_name} });
        $q->{vars} = $q->{subtype} eq 'check'
            ? [ map { [ "${name}_$_->[0]", 'check' ] } @{ $q->{options} } ]
            : [ [ $name, 'one' ] ];
    }
    elsif ($kind eq 'numeric' || $kind eq 'openend') {
        $q->{vars} = [ [ $name, 'one' ] ];
    }
    return $q;
}

# The list section holds the lists in the study's order, without names; the program writes their
# names, one a line in that order, beside the questionnaire (STUDY_lists.txt). Returns them by name.
sub list_names {
    my ($lists, $file) = @_;
    open my $fh, '<:encoding(UTF-8)', $file or return {};
    chomp(my @names = <$fh>);
    close $fh;
    s/\r$// for @names;
    return { map { $names[$_] => $lists->[$_] } grep { defined $names[$_] } 0 .. $#$lists };
}

# [value, text] of a list's items; the lists are keyed by name.
sub list_items {
    my ($lists, $name) = @_;
    my $list = $lists->{ $name // '' };
    return [] unless $list;
    $list = $lists->{ $list->{ $K{parent} } } if !$list->{ $K{items} } && $list->{ $K{parent} };
    my $i = 0;
    return [ map { [ $_->{ $K{value} } // ++$i, $_->{ $K{text} } // '' ] } @{ $list->{ $K{items} } || [] } ];
}

sub read_form {
    my $data = $ENV{QUERY_STRING} || '';
    $data =~ s/^\?//;
    if (($ENV{REQUEST_METHOD} || '') eq 'POST' && $ENV{CONTENT_LENGTH}) {
        read(STDIN, my $body, $ENV{CONTENT_LENGTH});
        $data .= '&' . $body;
    }
    my %form;
    for (split /[&;]/, $data) {
        my ($k, $v) = map { my $s = $_ // ''; $s =~ tr/+/ /; $s =~ s/%([0-9A-Fa-f]{2})/chr hex $1/ge; $s } split /=/, $_, 2;
        $form{$k} = $v if length $k;
    }
    return %form;
}

# Opens the data file, creating the table, or adding the columns the questionnaire has gained.
sub open_data {
    my ($file, $table, $pages) = @_;
    my $dbh = DBI->connect("dbi:SQLite:dbname=$file", '', '', { RaiseError => 1, AutoCommit => 1 });
    $dbh->do("CREATE TABLE IF NOT EXISTS `$table` (`sys_RespNum` INTEGER PRIMARY KEY AUTOINCREMENT, "
        . "`sys_StartTime` INTEGER, `sys_EndTime` INTEGER, `sys_RespStatus` INTEGER)");
    # The respondents' constructed lists (none in the stand-in), which CAPI accumulation reads.
    $dbh->do("CREATE TABLE IF NOT EXISTS `${study}_clists` (`sys_RespNum` INTEGER, `list_name` TEXT, `value` TEXT)");
    my %have = map { $_->[1] => 1 } @{ $dbh->selectall_arrayref("PRAGMA table_info(`$table`)") };
    for my $var (map { @{ $_->{vars} } } map { @$_ } @$pages) {
        $dbh->do("ALTER TABLE `$table` ADD COLUMN `$var->[0]` TEXT") unless $have{ $var->[0] }++;
    }
    return $dbh;
}

# Stores the page's posted answers; a check box not posted is stored as 0.
sub store_answers {
    my ($quests, $resp) = @_;
    my (@cols, @vals);
    for my $var (map { @{ $_->{vars} } } @$quests) {
        my ($col, $how) = @$var;
        next unless exists $in{$col} || $how eq 'check';
        push @cols, "`$col`=?";
        push @vals, $how eq 'check' ? ($in{$col} ? 1 : 0) : $in{$col};
    }
    $dbh->do("UPDATE `${study}_data1` SET " . join(',', @cols) . " WHERE sys_RespNum=?", undef, @vals, $resp) if @cols;
}

sub esc {
    my ($s) = @_;
    $s = '' unless defined $s;
    $s =~ s/&/&amp;/g; $s =~ s/</&lt;/g; $s =~ s/>/&gt;/g; $s =~ s/"/&quot;/g;
    return $s;
}

sub text_of { my ($line) = @_; return ref $line ? ($line->{ $K{text} } // '') : ''; }

sub print_page {
    my ($quests, $resp, $page, $last) = @_;
    my ($html, $xml) = ('', '');
    for my $q (@$quests) {
        my ($h, $x) = render($q);
        $html .= qq{<div class="question" id="q_$q->{name}">\n} . ($test[3] ? '<div class="qname">' . esc($q->{name}) . "</div>\n" : '')
            . join('', map { my $t = text_of($q->{detail}{ $K{$_} }); $t ne '' ? qq{<div class="$_">$t</div>\n} : '' } qw(header1 header2 body))
            . $h . (text_of($q->{detail}{ $K{footer} }) ne '' ? qq{<div class="footer">} . text_of($q->{detail}{ $K{footer} }) . "</div>\n" : '')
            . "</div>\n";
        $xml .= "<field><name>" . esc($q->{name}) . "</name>$x</field>";
    }
    my $script = esc($ENV{SCRIPT_NAME} || 'survey.pl');
    print "Content-Type: text/html; charset=utf-8\r\n\r\n";
    print "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" . esc($study) . "</title></head><body>\n";
    if ($last && !@$quests) {
        print qq{<div id="zv_finished">Thank you. Your answers have been recorded.</div>\n};
    }
    elsif ($last) {
        print $html, qq{<div id="zv_finished"></div>\n};
    }
    else {
        print qq{<form method="post" action="$script">\n<input type="hidden" name="zv_resp" value="$resp">\n},
            qq{<input type="hidden" name="zv_page" value="$page">\n<input type="hidden" name="zv_test" value="} . esc($in{zv_test} // '') . qq{">\n}, $html, qq{<input type="submit" value="Next">\n</form>\n};
    }
    print qq{<script type="text/xml" id="zv_fields"><fields>$xml</fields></script>\n</body></html>\n};
}

# The question's form fields and its data-field description (CDataGeneratorResponder's elements).
sub render {
    my ($q) = @_;
    my ($n, $d) = (esc($q->{name}), $q->{detail});
    my $req = $d->{ $K{required} } ? 'true' : 'false';
    my $num = sub { my $v = $d->{ $K{$_[0]} }; defined $v && $v =~ /^\s*-?[\d.]+\s*$/ ? $v + 0 : $_[1] };
    if ($q->{kind} eq 'select') {
        my @opt = @{ $q->{options} };
        my $sub = $q->{subtype};
        my $x = "<type>select</type><subtype>$sub</subtype><required>$req</required><indices>"
            . join(',', map { esc($_->[0]) } @opt) . "</indices>";
        if ($sub eq 'combo') {
            return (qq{<select name="$n"><option value=""></option>} . join('', map { '<option value="' . esc($_->[0]) . "\">$_->[1]</option>" } @opt) . "</select>\n", $x);
        }
        if ($sub eq 'check') {
            $x .= '<min>' . $num->('min', '') . '</min><max>' . $num->('max', '') . '</max><exclusiveindices></exclusiveindices>';
            return (join('', map { qq{<label><input type="checkbox" name="${n}_} . esc($_->[0]) . qq{" value="1"> $_->[1]</label><br>\n} } @opt), $x);
        }
        return (join('', map { qq{<label><input type="radio" name="$n" value="} . esc($_->[0]) . qq{"> $_->[1]</label><br>\n} } @opt), $x);
    }
    if ($q->{kind} eq 'numeric') {
        my $dec = $d->{ $K{decimal} } ? 'true' : 'false';
        my $x = "<type>numeric</type><required>$req</required><decimal>$dec</decimal><min>" . $num->('min', 0)
            . '</min><max>' . $num->('max', 100) . '</max>';
        $x .= '<na>' . esc($d->{ $K{na} }) . '</na>' if defined $d->{ $K{na} };
        return (qq{<input type="text" name="$n">\n}, $x);
    }
    if ($q->{kind} eq 'openend') {
        my ($min, $max) = ($num->('min', 0), $num->('max', 255));
        my $x = "<type>openend</type><required>" . ($min > 0 ? 'true' : 'false') . "</required><min>$min</min><max>$max</max>";
        return ($d->{ $K{type} } && $d->{ $K{type} } eq 'free'
            ? qq{<textarea name="$n" maxlength="$max"></textarea>\n}
            : qq{<input type="text" name="$n" maxlength="$max">\n}, $x);
    }
    return ('', $q->{kind} eq 'terminate' ? '<type>terminate</type>' : '<type>text/filler</type>');
}
