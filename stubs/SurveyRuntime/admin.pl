#!/usr/bin/perl
# Stands in for the admin module of the survey runtime (its CGI script on the web server): shows the
# study's respondents and their answers as survey.pl stored them in admin/STUDY.sqlite, table
# STUDY_data1 (complete: sys_RespStatus 5, incomplete: 2). Needs DBI and DBD::SQLite.
use strict;
use warnings;
use DBI;
use DBD::SQLite;
use File::Basename qw(dirname);

my $admin = dirname($ENV{SCRIPT_FILENAME} || $0) . '/admin';
my ($qst) = glob("$admin/*_qst.cgi");
die "No questionnaire (*_qst.cgi) in $admin\n" unless $qst;
open my $fh, '<:raw', $qst or die "$qst: $!\n";
my ($study) = split /,/, scalar <$fh>;
close $fh;

sub esc { my ($s) = @_; $s = '' unless defined $s; $s =~ s/&/&amp;/g; $s =~ s/</&lt;/g; $s =~ s/>/&gt;/g; return $s; }

my ($cols, $rows) = ([], []);
if (-e "$admin/$study.sqlite") {
    my $dbh = DBI->connect("dbi:SQLite:dbname=$admin/$study.sqlite", '', '', { RaiseError => 1, sqlite_open_flags => DBD::SQLite::OPEN_READONLY() });
    my $sth = $dbh->prepare("SELECT * FROM `${study}_data1` ORDER BY sys_RespNum");
    $sth->execute;
    ($cols, $rows) = ($sth->{NAME}, $sth->fetchall_arrayref);
    $dbh->disconnect;
}
my $complete = grep { ($_->[3] // 0) == 5 } @$rows;

print "Content-Type: text/html; charset=utf-8\r\n\r\n";
print "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>", esc($study), " - Admin Module</title></head><body>\n";
print "<h1>", esc($study), "</h1>\n<p>Respondents: ", scalar(@$rows), " (complete: $complete, incomplete: ", @$rows - $complete, ")</p>\n";
print "<table border=\"1\"><tr>", (map { '<th>' . esc($_) . '</th>' } @$cols), "</tr>\n";
print "<tr>", (map { '<td>' . esc($_) . '</td>' } @$_), "</tr>\n" for @$rows;
print "</table>\n</body></html>\n";
